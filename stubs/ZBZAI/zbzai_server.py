# Stand-in for ZBZAI's server script, which is not part of this repository. Setup only checks that
# this file exists: it marks a folder as a ZBZAI install.
